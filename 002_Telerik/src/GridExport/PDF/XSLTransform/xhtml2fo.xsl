<?xml version="1.0" encoding="utf-8"?>
<!-- Transforms the XHTML of a grid export into XSL-FO: one page master and page sequence, the
     head's title as a block, each table as an fo:table with the fonts, colours and alignment
     that the table, its rows and cells carry. -->
<xsl:stylesheet version="1.0"
    xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
    xmlns:fo="http://www.w3.org/1999/XSL/Format"
    xmlns:h="http://www.w3.org/1999/xhtml"
    exclude-result-prefixes="h">

  <xsl:output method="xml" encoding="utf-8" indent="no"/>

  <xsl:param name="page-width" select="'210mm'"/>
  <xsl:param name="page-height" select="'297mm'"/>
  <xsl:param name="page-margin-top" select="'20mm'"/>
  <xsl:param name="page-margin-bottom" select="'20mm'"/>
  <xsl:param name="page-margin-left" select="'20mm'"/>
  <xsl:param name="page-margin-right" select="'20mm'"/>
  <xsl:param name="page-header-margin" select="'0mm'"/>
  <xsl:param name="page-footer-margin" select="'0mm'"/>

  <xsl:template match="/">
    <fo:root>
      <fo:layout-master-set>
        <fo:simple-page-master master-name="page" page-width="{$page-width}" page-height="{$page-height}"
            margin-top="{$page-margin-top}" margin-bottom="{$page-margin-bottom}"
            margin-left="{$page-margin-left}" margin-right="{$page-margin-right}">
          <fo:region-body margin-top="{$page-header-margin}" margin-bottom="{$page-footer-margin}"/>
        </fo:simple-page-master>
      </fo:layout-master-set>
      <fo:page-sequence master-reference="page">
        <fo:flow flow-name="xsl-region-body">
          <xsl:apply-templates select="h:html/h:head/h:title[normalize-space(.) != '']"/>
          <xsl:apply-templates select="h:html/h:body//h:table"/>
        </fo:flow>
      </fo:page-sequence>
    </fo:root>
  </xsl:template>

  <xsl:template match="h:title | h:caption">
    <fo:block font-size="12pt" font-weight="bold" space-after="3mm">
      <xsl:value-of select="normalize-space(.)"/>
    </fo:block>
  </xsl:template>

  <xsl:template match="h:table">
    <xsl:apply-templates select="h:caption[normalize-space(.) != '']"/>
    <fo:table table-layout="fixed">
      <xsl:call-template name="style"/>
      <xsl:apply-templates select="h:col"/>
      <fo:table-body>
        <xsl:apply-templates select="h:tr"/>
      </fo:table-body>
    </fo:table>
  </xsl:template>

  <xsl:template match="h:col">
    <fo:table-column>
      <xsl:variable name="width" select="normalize-space(substring-before(substring-after(concat(@style, ';'), 'width:'), ';'))"/>
      <xsl:if test="$width != '' and $width != 'auto'">
        <xsl:attribute name="column-width"><xsl:value-of select="$width"/></xsl:attribute>
      </xsl:if>
    </fo:table-column>
  </xsl:template>

  <xsl:template match="h:tr">
    <fo:table-row>
      <xsl:call-template name="style"/>
      <xsl:apply-templates select="h:td | h:th"/>
    </fo:table-row>
  </xsl:template>

  <xsl:template match="h:td | h:th">
    <fo:table-cell>
      <xsl:if test="@colspan">
        <xsl:attribute name="number-columns-spanned"><xsl:value-of select="@colspan"/></xsl:attribute>
      </xsl:if>
      <xsl:if test="self::h:th">
        <xsl:attribute name="font-weight">bold</xsl:attribute>
      </xsl:if>
      <xsl:call-template name="style"/>
      <fo:block><xsl:value-of select="."/></fo:block>
    </fo:table-cell>
  </xsl:template>

  <!-- The font size, weight, style, colour and background of the element's style attribute,
       and its align and valign attributes. -->
  <xsl:template name="style">
    <xsl:variable name="style" select="concat(';', translate(@style, ' ', ''))"/>
    <xsl:call-template name="style-property">
      <xsl:with-param name="style" select="$style"/>
      <xsl:with-param name="name" select="'font-size'"/>
    </xsl:call-template>
    <xsl:call-template name="style-property">
      <xsl:with-param name="style" select="$style"/>
      <xsl:with-param name="name" select="'font-weight'"/>
    </xsl:call-template>
    <xsl:call-template name="style-property">
      <xsl:with-param name="style" select="$style"/>
      <xsl:with-param name="name" select="'font-style'"/>
    </xsl:call-template>
    <xsl:call-template name="style-property">
      <xsl:with-param name="style" select="$style"/>
      <xsl:with-param name="name" select="'color'"/>
    </xsl:call-template>
    <xsl:call-template name="style-property">
      <xsl:with-param name="style" select="$style"/>
      <xsl:with-param name="name" select="'background-color'"/>
    </xsl:call-template>
    <xsl:if test="@align">
      <xsl:attribute name="text-align"><xsl:value-of select="@align"/></xsl:attribute>
    </xsl:if>
    <xsl:if test="@valign">
      <xsl:attribute name="display-align">
        <xsl:choose>
          <xsl:when test="@valign = 'top'">before</xsl:when>
          <xsl:when test="@valign = 'bottom'">after</xsl:when>
          <xsl:otherwise>center</xsl:otherwise>
        </xsl:choose>
      </xsl:attribute>
    </xsl:if>
  </xsl:template>

  <xsl:template name="style-property">
    <xsl:param name="style"/>
    <xsl:param name="name"/>
    <xsl:variable name="value" select="substring-before(substring-after($style, concat(';', $name, ':')), ';')"/>
    <xsl:if test="$value != ''">
      <xsl:attribute name="{$name}"><xsl:value-of select="$value"/></xsl:attribute>
    </xsl:if>
  </xsl:template>
</xsl:stylesheet>
